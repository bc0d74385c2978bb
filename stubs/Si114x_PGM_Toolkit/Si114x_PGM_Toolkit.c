/*
 * Stand-in for the Si114x_PGM_Toolkit bus library and the Si114x sensor behind it.
 * It is not the real library: each handle 0-15 reaches one simulated chip with 64 registers
 * and 32 parameters that senses no light. A command written to COMMAND runs at once, and a
 * measurement queues the sample that the data registers hold. Built into
 * libSi114x_PGM_Toolkit.so, which Mono loads for Si114x_PGM_Toolkit.dll.
 */
#include <string.h>

#define HANDLES 16
#define QUEUE_SIZE 16

#define PART_ID 0x00
#define SEQ_ID 0x02
#define PARAM_WR 0x17
#define COMMAND 0x18
#define RESPONSE 0x20
#define IRQ_STATUS 0x21
#define DATA 0x22
#define PARAM_RD 0x2E

#define CHLIST 0x01
#define PS_ADC_GAIN 0x0B
#define ALS_VIS_ADC_GAIN 0x11
#define ALS_IR_ADC_GAIN 0x1E

#define EN_ALS_VIS 0x10
#define EN_ALS_IR 0x20
#define ALS_INT 0x01
#define INVALID_SETTING 0x80

/* Same field order as the driver's IRQ_SAMPLE. */
typedef struct {
    unsigned char irq_status;
    unsigned short data[6];
} sample;

typedef struct {
    int powered;
    unsigned char reg[64];
    unsigned char param[32];
    sample queue[QUEUE_SIZE];
    int queued;
} chip;

static chip chips[HANDLES];

static void power_on(chip *c)
{
    memset(c, 0, sizeof(*c));
    c->powered = 1;
    c->reg[PART_ID] = 0x45;   /* Si1145: UV, one LED */
    c->reg[SEQ_ID] = 0x08;
}

static chip *device(int handle)
{
    if (handle < 0 || handle >= HANDLES) {
        return NULL;
    }
    if (!chips[handle].powered) {
        power_on(&chips[handle]);
    }
    return &chips[handle];
}

/* One measurement of the channels that CHLIST enables; 0 when a setting is invalid. */
static int measure(chip *c, int ps, int als)
{
    unsigned char *p = c->param, status = 0;
    int i;

    for (i = 0; ps && i < 3; i++) {
        if (p[CHLIST] & (1 << i)) {
            if (p[PS_ADC_GAIN] > 7) {
                return 0;
            }
            status |= 0x04 << i;
        }
    }
    if (als) {
        if (((p[CHLIST] & EN_ALS_VIS) && p[ALS_VIS_ADC_GAIN] > 7) ||
            ((p[CHLIST] & EN_ALS_IR) && p[ALS_IR_ADC_GAIN] > 7)) {
            return 0;
        }
        status |= ALS_INT;
    }
    c->reg[IRQ_STATUS] = status;
    if (c->queued < QUEUE_SIZE) {
        sample *s = &c->queue[c->queued++];
        s->irq_status = status;
        for (i = 0; i < 6; i++) {
            s->data[i] = c->reg[DATA + 2 * i] | (c->reg[DATA + 2 * i + 1] << 8);
        }
    }
    return 1;
}

static void run(chip *c, unsigned char command)
{
    unsigned char *value = &c->param[command & 0x1F];
    int ps = command & 0x01, als = command & 0x02;

    if (command == 0x00) {
        c->reg[RESPONSE] = 0;
        return;
    }
    if (command == 0x01) {
        power_on(c);
        return;
    }
    if (command >= 0x80) {
        switch (command & 0xE0) {
        case 0xA0: *value = c->reg[PARAM_WR]; break;
        case 0xC0: *value &= c->reg[PARAM_WR]; break;
        case 0xE0: *value |= c->reg[PARAM_WR]; break;
        }
        c->reg[PARAM_RD] = *value;
    } else if (command == 0x02) {
        /* BUSADDR: the bus address is not simulated */
    } else if (command < 0x05 || command > 0x0F || (ps == 0 && als == 0)) {
        c->reg[RESPONSE] = INVALID_SETTING;
        return;
    } else if ((command & 0x0C) != 0x08 && !measure(c, ps, als)) {   /* FORCE and AUTO, not PAUSE */
        c->reg[RESPONSE] = INVALID_SETTING;
        return;
    }
    c->reg[RESPONSE] = (c->reg[RESPONSE] + 1) % 16;
}

short PT_i2c_smbus_read_byte_data(int device_handle, unsigned char command)
{
    chip *c = device(device_handle);
    if (c == NULL || command >= sizeof(c->reg)) {
        return -1;
    }
    return c->reg[command];
}

short PT_i2c_smbus_write_byte_data(int device_handle, unsigned char command, unsigned char data)
{
    chip *c = device(device_handle);
    if (c == NULL || command >= sizeof(c->reg)) {
        return -1;
    }
    c->reg[command] = data;
    if (command == COMMAND) {
        run(c, data);
    }
    return 0;
}

short PT_i2c_smbus_read_i2c_block_data(int device_handle, unsigned char command, unsigned char length, unsigned char *values)
{
    int i;
    for (i = 0; i < length; i++) {
        short result = PT_i2c_smbus_read_byte_data(device_handle, command + i);
        if (result < 0) {
            return result;
        }
        values[i] = (unsigned char)result;
    }
    return length;
}

short PT_i2c_smbus_write_i2c_block_data(int device_handle, unsigned char command, unsigned char length, unsigned char *values)
{
    int i;
    for (i = 0; i < length; i++) {
        if (PT_i2c_smbus_write_byte_data(device_handle, command + i, values[i]) < 0) {
            return -1;
        }
    }
    return 0;
}

short PT_si114x_irq_queue_pop(int device_handle, sample *out)
{
    chip *c = device(device_handle);
    if (c == NULL || c->queued == 0) {
        return -1;
    }
    *out = c->queue[0];
    c->queued--;
    memmove(c->queue, c->queue + 1, c->queued * sizeof(sample));
    return 0;
}
